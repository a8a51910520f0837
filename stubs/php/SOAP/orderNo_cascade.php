<?php
// Stand-in for the outside PHP ordering API's SOAP/orderNo_cascade.php, which passes a pending order on.
// Records ORDER_NO in stubs/run/cascade.log and answers SUCCESS; with no ORDER_NO it answers FAILED.
$order = $_GET['ORDER_NO'] ?? '';
if ($order === '') {
    echo 'FAILED: no ORDER_NO';
    return;
}
file_put_contents(__DIR__ . '/../../run/cascade.log', $order . "\n", FILE_APPEND | LOCK_EX);
echo 'SUCCESS';
